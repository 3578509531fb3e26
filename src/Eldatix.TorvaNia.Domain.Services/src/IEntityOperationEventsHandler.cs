/*
 * Declares callbacks for entity add, update and delete, plus GetDisabler, which returns a
 * disposable and takes a runOnDispose flag.
 */
using System;
using Eldatix.TorvaNia.Domain.Model;

namespace Eldatix.TorvaNia.Domain.Services
{
    public interface IEntityOperationEventsHandler
    {
        void OnEntityAdded(IEntity entity);

        void OnEntityUpdated(IEntity entity);

        void OnEntityDeleted(string id);

        IDisposable GetDisabler(bool runOnDispose = false);
    }
}
