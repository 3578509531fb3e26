/*
 * Sends shop-floor daily-use events to a notification service. Each public Notify method packs its
 * arguments into a parameter object and posts it to a route built from its own method name under
 * "/Notifications/". Synchronous methods go through PostNotification. Asynchronous ones go through
 * PostNotificationAsync, which removes "Async" from the name, so both kinds produce routes of the
 * same shape. The base address, token provider and hub paths are passed to NotificationClientBase,
 * which does the actual posting. A shared instance, built on first use from ConnectivitySettings
 * and the shop-floor token provider, is exposed through Instance. The public constructor allows
 * clients aimed at other addresses.
 */
namespace Eldatix.TorvaNia.Notifications.Client.DailyUse
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using Configuration;
    using Contracts;
    using Security;
    using Security.Contracts;
    using TorvaNia.Notifications.Parameters;

    public class DailyUseNotificationClient : NotificationClientBase, IDailyUseNotificationClient
    {
        /// <summary>
        /// Route prefix used by every notification, giving "/Notifications/{method name}".
        /// </summary>
        private const string ControllerName = "Notifications";

        /// <summary>
        /// Hub paths passed to the base class: "/DailyUseNotification" first, then any alternative
        /// paths from ConnectivitySettings; a null setting adds nothing. The settings are read
        /// once, when the type's static fields are initialized, so later changes to them do not
        /// reach this array.
        /// </summary>
        private static readonly string[] AllApis = new[] { "/DailyUseNotification" }
            .Concat(ConnectivitySettings.Instance.SignalRCoreHubAlternativePaths ?? Enumerable.Empty<string>())
            .ToArray();

        /// <summary>
        /// Lazy&lt;T&gt; built with only a factory is thread-safe, so concurrent first reads of
        /// Instance still construct one client. If construction throws, Lazy keeps the exception
        /// and rethrows it on every later access.
        /// </summary>
        private static readonly Lazy<IDailyUseNotificationClient> _instance =
            new Lazy<IDailyUseNotificationClient>(
                () =>
                new DailyUseNotificationClient(
                    ConnectivitySettings.Instance.ShopFloorInterfaceBaseUri,
                    TokenProviderFactory.ShopFloorInterfaceInstance, AllApis));

        /// <summary>
        /// The first read creates the client from the shop-floor base URI and token provider; every
        /// later read returns that same object.
        /// </summary>
        public static IDailyUseNotificationClient Instance
        {
            get
            {
                return _instance.Value;
            }
        }

        /// <summary>
        /// Forwards all three arguments unchanged to NotificationClientBase; with params, callers
        /// may list hub paths inline or pass an array, as the shared instance does with AllApis.
        /// </summary>
        public DailyUseNotificationClient(
            string baseAddress,
            ITokenProvider tokenProvider,
            params string[] notificationApis)
            : base(baseAddress, tokenProvider, notificationApis)
        {
        }

        /// <summary>
        /// CallerMemberName fills method with the name of the calling member, so NotifyDoorOpened
        /// posts to "/Notifications/NotifyDoorOpened". Renaming a public Notify method therefore
        /// changes its route. The call must also come straight from that method, because a call
        /// through another helper would send the helper's name instead.
        /// </summary>
        private void PostNotification<T>(T data, [CallerMemberName] string method = null)
        {
            // Every caller passes a non-string payload, so this call binds to the base class's
            // route-and-payload overload and not back to this generic, which would need a string
            // as its second argument.
            this.PostNotification($"/{ControllerName}/{method}", data);
        }

        /// <summary>
        /// Naming works the same way, except "Async" is removed first: NotifyDeviceLockedAsync
        /// posts to "/Notifications/NotifyDeviceLocked". Replace removes every occurrence of
        /// "Async" in the name, not only a trailing one. The cancellation token goes to the base
        /// call, and its task is returned without being awaited here.
        /// </summary>
        private Task PostNotificationAsync<T>(T data, CancellationToken cancellationToken, [CallerMemberName] string method = null)
        {
            return this.PostNotificationAsync($"/{ControllerName}/{method.Replace("Async", string.Empty)}", data, cancellationToken);
        }

        /// <summary>
        /// Events that send EmptyParameter carry no data; the route alone tells the receiver which
        /// event happened.
        /// </summary>
        public void NotifyDispenseStarted()
        {
            this.PostNotification(new EmptyParameter());
        }

        /// <summary>
        /// The InProgress, Completed, Cancelled, Failed and FailedMissingPosition methods all build
        /// the same ItemLocationParameter from the same four arguments. The receiver can tell them
        /// apart only by route. The nullable count is copied into Count as given, including null.
        /// </summary>
        public void NotifyItemDispenseInProgress(string itemId, string locationId, string locationRule, int? count)
        {
            this.PostNotification(new ItemLocationParameter
                                  {
                                      ItemId = itemId,
                                      LocationId = locationId,
                                      LocationRule = locationRule,
                                      Count = count,
                                  });
        }

        public void NotifyItemDispenseCompleted(string itemId, string locationId, string locationRule, int? count)
        {
            this.PostNotification(new ItemLocationParameter
                                  {
                                      ItemId = itemId,
                                      LocationId = locationId,
                                      LocationRule = locationRule,
                                      Count = count,
                                  });
        }

        public void NotifyItemDispenseCancelled(string itemId, string locationId, string locationRule, int? count)
        {
            this.PostNotification(new ItemLocationParameter
                                  {
                                      ItemId = itemId,
                                      LocationId = locationId,
                                      LocationRule = locationRule,
                                      Count = count,
                                  });
        }

        public void NotifyItemDispenseFailed(string itemId, string locationId, string locationRule, int? count)
        {
            this.PostNotification(new ItemLocationParameter
                                  {
                                      ItemId = itemId,
                                      LocationId = locationId,
                                      LocationRule = locationRule,
                                      Count = count,
                                  });
        }

        public void NotifyItemDispenseFailedMissingPosition(string itemId, string locationId, string locationRule, int? count)
        {
            this.PostNotification(new ItemLocationParameter
                                  {
                                      ItemId = itemId,
                                      LocationId = locationId,
                                      LocationRule = locationRule,
                                      Count = count,
                                  });
        }

        public void NotifyDispensingAreaOpened()
        {
            this.PostNotification(new EmptyParameter());
        }

        /// <summary>
        /// eventContext is typed as object and placed in DataContext without being checked.
        /// </summary>
        public void NotifyDispenseFinished(object eventContext)
        {
            this.PostNotification(new DataContextParameter
                                  {
                                      DataContext = eventContext,
                                  });
        }

        /// <summary>
        /// Only the item and location are set, so LocationRule and Count keep their default values
        /// in the payload.
        /// </summary>
        public void NotifyFetchInProgress(string itemId, string locationId)
        {
            this.PostNotification(new ItemLocationParameter
                                  {
                                      ItemId = itemId,
                                      LocationId = locationId,
                                  });
        }

        public void NotifyLocationUnlocked(string itemId, string locationId, string locationRule)
        {
            this.PostNotification(new ItemLocationParameter
                                  {
                                      ItemId = itemId,
                                      LocationId = locationId,
                                      LocationRule = locationRule,
                                  });
        }

        public void NotifyLocationLocked(string itemId, string locationId, string locationRule)
        {
            this.PostNotification(new ItemLocationParameter
                                  {
                                      ItemId = itemId,
                                      LocationId = locationId,
                                      LocationRule = locationRule,
                                  });
        }

        /// <summary>
        /// Among the location events, only this one also fills DataContext on the
        /// ItemLocationParameter, using eventContext.
        /// </summary>
        public void NotifyLocationClosed(string itemId, string locationId, string locationRule, object eventContext)
        {
            this.PostNotification(new ItemLocationParameter
                                  {
                                      ItemId = itemId,
                                      LocationId = locationId,
                                      LocationRule = locationRule,
                                      DataContext = eventContext,
                                  });
        }

        /// <summary>
        /// Uses LocationCodeParameter so that the code can be sent in Code alongside the item,
        /// location and rule.
        /// </summary>
        public void NotifyLocationCode(string itemId, string locationId, string locationRule, string code)
        {
            this.PostNotification(new LocationCodeParameter
                                  {
                                      ItemId = itemId,
                                      LocationId = locationId,
                                      LocationRule = locationRule,
                                      Code = code,
                                  });
        }

        public void NotifyLocationOpened(string itemId, string locationId, string locationRule)
        {
            this.PostNotification(new ItemLocationParameter
                                  {
                                      ItemId = itemId,
                                      LocationId = locationId,
                                      LocationRule = locationRule,
                                  });
        }

        /// <summary>
        /// The finish-start and finish-completed events send the same StorageDeviceParameter; only
        /// their routes differ.
        /// </summary>
        public void NotifyFinishStarted(string storageDeviceId)
        {
            this.PostNotification(new StorageDeviceParameter
                                  {
                                      StorageDeviceId = storageDeviceId,
                                  });
        }

        public void NotifyFinishCompleted(string storageDeviceId)
        {
            this.PostNotification(new StorageDeviceParameter
                                  {
                                      StorageDeviceId = storageDeviceId,
                                  });
        }

        public void NotifyVendingMachineActionCanceled()
        {
            this.PostNotification(new EmptyParameter());
        }

        /// <summary>
        /// The message and the data dictionary go into MachineErrorParameter as they are passed in.
        /// </summary>
        public void NotifyVendingMachineError(string message, Dictionary<string, string> data)
        {
            this.PostNotification(new MachineErrorParameter
                                  {
                                      Message = message,
                                      Data = data,
                                  });
        }

        /// <summary>
        /// The path argument travels in the Message field of StorageDeviceTextParameter, next to
        /// the storage device id.
        /// </summary>
        public void NotifyRescanConfigurationFinished(string path, string storageDeviceId)
        {
            this.PostNotification(new StorageDeviceTextParameter
                                  {
                                      Message = path,
                                      StorageDeviceId = storageDeviceId,
                                  });
        }

        /// <summary>
        /// NotifyTakePressed and NotifyReturnPressed send identical LocationParameter payloads, so
        /// the route is what distinguishes take from return.
        /// </summary>
        public void NotifyTakePressed(string locationId)
        {
            this.PostNotification(new LocationParameter
                                  {
                                      LocationId = locationId,
                                  });
        }

        public void NotifyReturnPressed(string locationId)
        {
            this.PostNotification(new LocationParameter
                                  {
                                      LocationId = locationId,
                                  });
        }

        /// <summary>
        /// CustomerId is read from Thread.CurrentPrincipal on the calling thread while the
        /// parameter is built, before the post starts. The caller's principal must therefore
        /// already be set when this method is called.
        /// </summary>
        public Task NotifyDeviceStructureChangedAsync(string deviceId, CancellationToken cancellationToken)
        {
            return this.PostNotificationAsync(
                new DeviceParameter
                {
                    DeviceId = deviceId,
                    CustomerId = Thread.CurrentPrincipal.GetCustomerId(),
                }, cancellationToken);
        }

        /// <summary>
        /// syncDate goes into Date, so the payload also carries when synchronization finished; the
        /// route is "/Notifications/NotifySynchronizationFinished".
        /// </summary>
        public Task NotifySynchronizationFinishedAsync(string deviceId, DateTimeOffset syncDate, CancellationToken cancellationToken)
        {
            return this.PostNotificationAsync(
                new DeviceParameter
                {
                    DeviceId = deviceId,
                    CustomerId = Thread.CurrentPrincipal.GetCustomerId(),
                    Date = syncDate,
                }, cancellationToken);
        }

        /// <summary>
        /// Same payload shape as the structure-changed event, with the customer taken from the
        /// current principal and Date left unset.
        /// </summary>
        public Task NotifySynchronizationFailedAsync(string deviceId, CancellationToken cancellationToken)
        {
            return this.PostNotificationAsync(
                new DeviceParameter
                {
                    DeviceId = deviceId,
                    CustomerId = Thread.CurrentPrincipal.GetCustomerId(),
                }, cancellationToken);
        }

        /// <summary>
        /// Card data, Coges data, scanned text, fingerprint data and external-authentication
        /// failure all send a TextParameter with only Message set; their routes keep them apart.
        /// </summary>
        public void NotifyCardData(string text)
        {
            this.PostNotification(new TextParameter
                                  {
                                      Message = text,
                                  });
        }

        public void NotifyCogesData(string text)
        {
            this.PostNotification(new TextParameter
                                  {
                                      Message = text,
                                  });
        }

        public void NotifyScannedText(string text)
        {
            this.PostNotification(new TextParameter
                                  {
                                      Message = text,
                                  });
        }

        /// <summary>
        /// Builds one LocationParameter per id and posts them together as a single array. An empty
        /// array posts an empty array. A null locationIds makes Select throw ArgumentNullException
        /// before anything is posted.
        /// </summary>
        public void NotifySelectedLocations(string[] locationIds)
        {
            this.PostNotification(locationIds.Select(x => new LocationParameter
                                                           {
                                                               LocationId = x,
                                                           }).ToArray());
        }

        /// <summary>
        /// Sends the selected module id in a ModuleParameter.
        /// </summary>
        public void NotifySelectedModule(string moduleId)
        {
            this.PostNotification(new ModuleParameter
                                  {
                                      ModuleId = moduleId,
                                  });
        }

        public void NotifyCogesRemoved()
        {
            this.PostNotification(new EmptyParameter());
        }

        public void NotifyUpdateAvailable()
        {
            this.PostNotification(new EmptyParameter());
        }

        public void NotifyUpdateNotAvailable()
        {
            this.PostNotification(new EmptyParameter());
        }

        public void NotifyUpdateStarted()
        {
            this.PostNotification(new EmptyParameter());
        }

        /// <summary>
        /// key is placed in UserName and password in Message of UserTextParameter.
        /// </summary>
        public void NotifyExternalAuthentication(string key, string password)
        {
            this.PostNotification(new UserTextParameter
                                  {
                                      UserName = key, Message = password,
                                  });
        }
        /// <summary>
        /// The failure message goes into a plain TextParameter, with no user name attached.
        /// </summary>
        public void NotifyExternalAuthenticationFailed(string message)
        {
            this.PostNotification(new TextParameter
                                  {
                                      Message = message,
                                  });
        }

        /// <summary>
        /// Here customerId comes from the caller, unlike the structure and synchronization methods,
        /// which read it from the current principal.
        /// </summary>
        public Task NotifyDeviceLockedAsync(string deviceId, int customerId, CancellationToken cancellationToken)
        {
            return this.PostNotificationAsync(
                new DeviceParameter
                {
                    DeviceId = deviceId,
                    CustomerId = customerId,
                }, cancellationToken);
        }
        /// <summary>
        /// The route comes from this method's own name, "/Notifications/NotifyNotifyDeviceLocked",
        /// so it differs from the route of NotifyDeviceLockedAsync even though the payload is the
        /// same.
        /// </summary>
        public void NotifyNotifyDeviceLocked(string deviceId, int customerId)
        {
            this.PostNotification(new DeviceParameter
                                  {
                                      DeviceId = deviceId,
                                      CustomerId = customerId,
                                  });
        }

        /// <summary>
        /// Posts to "/Notifications/NotifyDeviceUnlocked" with the device and the caller-supplied
        /// customer.
        /// </summary>
        public Task NotifyDeviceUnlockedAsync(string deviceId, int customerId, CancellationToken cancellationToken)
        {
            return this.PostNotificationAsync(
                new DeviceParameter
                {
                    DeviceId = deviceId,
                    CustomerId = customerId,
                }, cancellationToken);
        }

        /// <summary>
        /// Sent synchronously, with the same DeviceParameter shape as the lock and unlock events.
        /// </summary>
        public void NotifyDeviceDeleted(string deviceId, int customerId)
        {
            this.PostNotification(new DeviceParameter
                                  {
                                      DeviceId = deviceId,
                                      CustomerId = customerId,
                                  });
        }

        /// <summary>
        /// Carries the customer id and user name in UserCustomerParameter.
        /// </summary>
        public void NotifyDemoToLiveTransitionStarted(int customerId, string userName)
        {
            this.PostNotification(new UserCustomerParameter
                                  {
                                      CustomerId = customerId,
                                      UserName = userName,
                                  });
        }

        /// <summary>
        /// The door and rolo open and close events each send only EmptyParameter.
        /// </summary>
        public void NotifyDoorOpened()
        {
            this.PostNotification(new EmptyParameter());
        }

        public void NotifyDoorClosed()
        {
            this.PostNotification(new EmptyParameter());
        }

        public void NotifyRoloOpened()
        {
            this.PostNotification(new EmptyParameter());
        }

        public void NotifyRoloClosed()
        {
            this.PostNotification(new EmptyParameter());
        }

        /// <summary>
        /// Wraps the long transaction id in TransactionIdParameter.
        /// </summary>
        public void NotifyModuleShown(long transactionId)
        {
            this.PostNotification(new TransactionIdParameter
                                  {
                                      TransactionId = transactionId,
                                  });
        }

        /// <summary>
        /// All four arguments are copied into CustomMessageParameter; tokens, type and severity are
        /// strings and are not checked here.
        /// </summary>
        public void NotifyCustomVendingMessage(string[] tokens, string messageType, string severity, Dictionary<string, string> data)
        {
            this.PostNotification(new CustomMessageParameter
                                  {
                                      Tokens = tokens,
                                      MessageType = messageType,
                                      Severity = severity,
                                      Data = data,
                                  });
        }

        /// <summary>
        /// The status is sent as free text in LocationStatusParameter, next to the location id.
        /// </summary>
        public void NotifyStockLocationStatusChanged(string locationId, string status)
        {
            this.PostNotification(new LocationStatusParameter
                                  {
                                      LocationId = locationId,
                                      Status = status,
                                  });
        }

        /// <summary>
        /// quantity is a non-nullable int, unlike the nullable Count in the dispense events, so a
        /// value is always sent.
        /// </summary>
        public void NotifyItemLocationAssignmentQuantityChanged(string itemId, string locationId, string locationRule, int quantity)
        {
            this.PostNotification(new ItemLocationQuantityParameter
                                  {
                                      ItemId = itemId,
                                      LocationId = locationId,
                                      LocationRule = locationRule,
                                      Quantity = quantity,
                                  });
        }

        /// <summary>
        /// UserEmptyParameter carries only the user name.
        /// </summary>
        public void NotifyUserInvalidated(string userName)
        {
            this.PostNotification(new UserEmptyParameter
                                  {
                                      UserName = userName,
                                  });
        }

        /// <summary>
        /// itemId goes into the Data field and reason into Message, alongside the user name.
        /// </summary>
        public void NotifyEmailSendFailed(string userName, string itemId, string reason)
        {
            this.PostNotification(new UserObjectMessageParameter
                                  {
                                      UserName = userName,
                                      Data = itemId,
                                      Message = reason,
                                  });
        }

        public void NotifyFingerprintData(string text)
        {
            this.PostNotification(new TextParameter
                                  {
                                      Message = text,
                                  });
        }

        /// <summary>
        /// Read failure and read success carry no data; only their routes differ.
        /// </summary>
        public void NotifyFingerprintReadFailed()
        {
            this.PostNotification(new EmptyParameter());
        }

        public void NotifyFingerprintReadSuccess()
        {
            this.PostNotification(new EmptyParameter());
        }
    }
}
