/*
 * Serves item notifications through the generic entity controller and adds two POST actions that
 * return notification message views. Each action first rejects an invalid model state with a 400
 * response whose body joins every model error message with commas. It then reads its arguments
 * from the OData action parameter dictionary and hands them to the daily-use notification service.
 * The service's results are materialised into arrays before they are returned.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Eldatix.TorvaNia.Application;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Services;
using Eldatix.TorvaNia.Stock.Contracts.DailyUse.Views;
using Eldatix.TorvaNia.Stock.Contracts.Services;
using Eldatix.TorvaNia.Stock.Contracts.Validation;

namespace Eldatix.TorvaNia.Stock.DailyUse.Controllers
{
    public class ItemNotificationsController : EntityController<Eldatix.TorvaNia.Stock.ItemNotification>
    {
        internal const string ItemIdParameterName = "itemIds";
        internal const string ListIdParameterName = "listId";
        internal const string NotificationTypesParameterName = "types";

        /// <summary>
        /// The base Service is cast to the daily-use interface on each use. If the injected service
        /// does not implement that interface, the cast throws InvalidCastException when either
        /// action runs.
        /// </summary>
        private IDailyUseItemNotificationService DailyUseService => (IDailyUseItemNotificationService) Service;

        public ItemNotificationsController(IItemNotificationService service, IItemNotificationValidationService validation) : base(service, validation)
        {
        }

        [HttpPost]
        public ItemNotificationMessagesView[] GetNotificationMessages([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(string.Join(", ", ModelState.Values.SelectMany(v => v.Errors).Select(x => x.ErrorMessage)))
                });
            }

            var itemIds = (System.Collections.Generic.IEnumerable<string>)parameters[ItemIdParameterName];
            // A missing "types" entry throws KeyNotFoundException. A null value survives the cast,
            // and ToArray then throws ArgumentNullException.
            var notificationTypes = ((System.Collections.Generic.IEnumerable<NotificationType>)parameters[NotificationTypesParameterName]).ToArray();
            return
                DailyUseService.GetNotificationMessages(itemIds.ToArray(), notificationTypes).ToArray();
        }

        [HttpPost]
        public ItemNotificationMessagesView[] GetActionListNotificationMessages([FromBody] ODataActionParameters parameters)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                {
                    Content = new StringContent(string.Join(", ", ModelState.Values.SelectMany(v => v.Errors).Select(x => x.ErrorMessage)))
                });
            }

            // A null listId passes through the cast unchanged and reaches the service as null.
            var listId = (string)parameters[ListIdParameterName];
            var notificationTypes = ((System.Collections.Generic.IEnumerable<NotificationType>)parameters[NotificationTypesParameterName]).ToArray();
            return
                DailyUseService.GetActionListNotificationMessages(listId, notificationTypes).ToArray();
        }
    }
}
