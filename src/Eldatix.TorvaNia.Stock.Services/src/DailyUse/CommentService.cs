/*
 * Records a user's comment about a device in two ways: it first has the daily-use notification
 * service email the comment with the item ids, then builds a comment event stamped with the device
 * name, current user identity and UTC time, and inserts it through the comment event service.
 */
using Eldatix.TorvaNia.Events.Contracts;
using Eldatix.TorvaNia.Events.Contracts.Services;
using Eldatix.TorvaNia.Security;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using System;
using System.Linq;
using System.Threading;

namespace Eldatix.TorvaNia.Stock.Services.DailyUse
{
    public class CommentService : ICommentService
    {
        private readonly ICommentEventService _commentEventService;
        private readonly IDeviceViewService _deviceService;
        private readonly IDailyUseItemNotificationService _itemNotificationService;

        public CommentService(
            ICommentEventService commentEventService, IDeviceViewService deviceService, IDailyUseItemNotificationService itemNotificationService)
        {
            _commentEventService = commentEventService;
            _deviceService = deviceService;
            _itemNotificationService = itemNotificationService;
        }

        public void SendComment(string type, string text, string deviceId, string transactionId, string[] itemIds)
        {
            _itemNotificationService.SendCommentEmail(type, deviceId, itemIds, text);
            // Single throws when no device or more than one device has this id; since the email
            // was sent on the line above, that case leaves an email with no stored event.
            DeviceInfoView device = _deviceService.GetDevicesView().Single(x => x.Id == deviceId);
            // Customer, user name, full name and role are read from Thread.CurrentPrincipal, so
            // the calling thread must carry the commenting user's principal.
            CommentEvent commentEvent = new CommentEvent()
            {
                Id = Guid.NewGuid().ToString(),
                Comment = text,
                CustomerId = Thread.CurrentPrincipal.GetCustomerId(),
                DeviceId = deviceId,
                DeviceName = device.Name,
                Severity = EventSeverity.Information,
                TimeStamp = DateTimeOffset.UtcNow,
                Type = EventType.Comment,
                Username = Thread.CurrentPrincipal.GetUserName(),
                UserFullName = Thread.CurrentPrincipal.GetUserFullName(),
                UserGroupName = Thread.CurrentPrincipal.GetRole(),
                TransactionId = transactionId
            };

            _commentEventService.Insert(commentEvent);
        }
    }
}
