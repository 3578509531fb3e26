/*
 * Builds device-level system events with a category, sub-category, module and message. The three
 * public factories differ only in the severity they pass to CreateSystemEvent: Information,
 * Critical for errors, or Warning. CreateSystemEvent fills a new SystemEvent with a GUID Id, a UTC
 * timestamp and EventType.System. The customer and user come from Thread.CurrentPrincipal unless a
 * user name or full name is given.
 */
using System;
using System.Threading;
using Eldatix.TorvaNia.Security;

namespace Eldatix.TorvaNia.Events.Contracts
{
    public class SystemEvent : DeviceEvent
    {
        public EventCategory Category { get; set; }
        public string SubCategory { get; set; }
        public string Module { get; set; }
        public string Message { get; set; }

        public static SystemEvent CreateSystemInfoEvent(EventCategory category, string module, string subCategory, string deviceId, string message, string userName = null, string userFullName = null)
        {
            return CreateSystemEvent(EventSeverity.Information, category, module, subCategory, deviceId, message, userName, userFullName);
        }

        public static SystemEvent CreateSystemErrorEvent(EventCategory category, string module, string subCategory, string deviceId, string message, string userName = null, string userFullName = null)
        {
            return CreateSystemEvent(EventSeverity.Critical, category, module, subCategory, deviceId, message, userName, userFullName);
        }

        public static SystemEvent CreateSystemWarningEvent(EventCategory category, string module, string subCategory, string deviceId, string message, string userName = null, string userFullName = null)
        {
            return CreateSystemEvent(EventSeverity.Warning, category, module, subCategory, deviceId, message, userName, userFullName);
        }

        private static SystemEvent CreateSystemEvent(EventSeverity severity, EventCategory category, string module, string subCategory, string deviceId, string message, string userName = null, string userFullName = null)
        {
            int customerId;
            // The success flag is not read, so CustomerId receives whatever the out value is;
            // because it is assigned from an int, it is never null on these events.
            Thread.CurrentPrincipal.TryGetCustomerId(out customerId);

            // A null userName or userFullName falls back to the principal's values, while an empty
            // string is kept as given. UserGroupName and TransactionId are left unset.
            var systemEvent = new SystemEvent
            {
                Id = Guid.NewGuid().ToString(),
                Category = category,
                SubCategory = subCategory,
                CustomerId = customerId,
                DeviceId = deviceId,
                Module = module,
                Severity = severity,
                TimeStamp = DateTimeOffset.UtcNow,
                Type = EventType.System,
                Username = userName ?? Thread.CurrentPrincipal.GetUserName(),
                UserFullName = userFullName ?? Thread.CurrentPrincipal.GetUserFullName(),
                Message = message
            };

            return systemEvent;
        }
    }
}
