using Eldatix.TorvaNia.Domain.Model;
using Eldatix.TorvaNia.Domain.Model.EventSource;

namespace Eldatix.TorvaNia.Domain.Services.EventSource
{
    /// <summary>
    /// Events the entity validation services write (implemented by the modules' event sources).
    /// </summary>
    public interface IEventSource
    {
        void InvalidEntityId(IIdentifyableType entity);

        void CannotModifyNonExistentEntity(IIdentifyableType entity, Operation operation);

        void CannotModifyNonExistentEntity(string entityId, Operation operation);

        void CannotProcessNullEntity(Operation operation);

        void CannotAddEntityWithNonUniqueId(IIdentifyableType entity);

        void CannotModifyEntityIdDuringUpdate(IIdentifyableType entity);
    }
}
