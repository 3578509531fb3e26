using System;
using System.Diagnostics.Tracing;
using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;
using Eldatix.TorvaNia.Domain.Services.EventSource;

namespace Eldatix.TorvaNia.Settings.Crosscutting
{
    /// <summary>
    /// Log of the settings services. Each [Event] method passes its own event id to WriteEvent.
    /// </summary>
    [EventSource(Name = "Eldatix-TorvaNia-Settings")]
    public sealed class SettingsEventSource : EventSource, IEventSource, IFailureEventSource
    {
        public static readonly SettingsEventSource Log = new SettingsEventSource();

        private SettingsEventSource()
        {
        }

        [Event(1, Message = "{0}", Level = EventLevel.Error)]
        public void Failure(string message)
        {
            WriteEvent(1, message);
        }

        [NonEvent]
        public void Failure(Exception exception)
        {
            Failure(exception?.ToString());
        }

        [Event(2, Message = "{0}", Level = EventLevel.Warning)]
        public void ConcurrencyConflict(string message)
        {
            WriteEvent(2, message);
        }

        [NonEvent]
        public void WebRequestFailure(int customerId, string userName, string address, Exception exception)
        {
            WebRequestFailed(customerId, userName, address, exception?.ToString());
        }

        [Event(3, Message = "Customer {0}, user {1}: request to {2} failed: {3}", Level = EventLevel.Error)]
        public void WebRequestFailed(int customerId, string userName, string address, string exception)
        {
            WriteEvent(3, customerId, userName, address, exception);
        }

        [NonEvent]
        public void InvalidEntityId(IIdentifyableType entity)
        {
            EntityRejected("InvalidEntityId", entity?.Id, null);
        }

        [NonEvent]
        public void CannotModifyNonExistentEntity(IIdentifyableType entity, Operation operation)
        {
            EntityRejected("CannotModifyNonExistentEntity", entity?.Id, operation.ToString());
        }

        [NonEvent]
        public void CannotModifyNonExistentEntity(string entityId, Operation operation)
        {
            EntityRejected("CannotModifyNonExistentEntity", entityId, operation.ToString());
        }

        [NonEvent]
        public void CannotProcessNullEntity(Operation operation)
        {
            EntityRejected("CannotProcessNullEntity", null, operation.ToString());
        }

        [NonEvent]
        public void CannotAddEntityWithNonUniqueId(IIdentifyableType entity)
        {
            EntityRejected("CannotAddEntityWithNonUniqueId", entity?.Id, null);
        }

        [NonEvent]
        public void CannotModifyEntityIdDuringUpdate(IIdentifyableType entity)
        {
            EntityRejected("CannotModifyEntityIdDuringUpdate", entity?.Id, null);
        }

        [Event(4, Message = "{0}: entity {1} ({2})", Level = EventLevel.Warning)]
        public void EntityRejected(string reason, string entityId, string operation)
        {
            WriteEvent(4, reason, entityId, operation);
        }

        [Event(5, Message = "News feed address {0} is invalid: {1}", Level = EventLevel.Warning)]
        public void NewsFeedAddressIsInvalid(string address, string result)
        {
            WriteEvent(5, address, result);
        }

        [Event(6, Message = "Setting {0} cannot be modified by an import", Level = EventLevel.Warning)]
        public void CustomerSettingCannotBeExternalyModified(string settingId)
        {
            WriteEvent(6, settingId);
        }

        [NonEvent]
        public void GridSettingsNameMustBeSpecified(int customerId, IIdentifyableType entity, Operation operation)
        {
            GridSettingsRejected("GridSettingsNameMustBeSpecified", customerId, entity?.Id, operation.ToString());
        }

        [NonEvent]
        public void GridSettingsGridNameMustBeSpecified(int customerId, IIdentifyableType entity, Operation operation)
        {
            GridSettingsRejected("GridSettingsGridNameMustBeSpecified", customerId, entity?.Id, operation.ToString());
        }

        [NonEvent]
        public void ExistingNameGridNameCombination(int customerId, IIdentifyableType entity, Operation operation)
        {
            GridSettingsRejected("ExistingNameGridNameCombination", customerId, entity?.Id, operation.ToString());
        }

        [Event(7, Message = "{0}: customer {1}, grid settings {2} ({3})", Level = EventLevel.Warning)]
        public void GridSettingsRejected(string reason, int customerId, string entityId, string operation)
        {
            WriteEvent(7, reason, customerId, entityId, operation);
        }
    }
}
